<?xml version="1.0" encoding="utf-8"?>
<!-- RSS 2.0 of the search results: the channel from the feed's parameters, one item per result. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:param name="FeedTitle" />
  <xsl:param name="FeedLink" />
  <xsl:param name="FeedDescription" />
  <xsl:param name="TTL" select="60" />
  <xsl:template match="/documentelement">
    <rss version="2.0">
      <channel>
        <title><xsl:value-of select="$FeedTitle" /></title>
        <link><xsl:value-of select="$FeedLink" /></link>
        <description><xsl:value-of select="$FeedDescription" /></description>
        <ttl><xsl:value-of select="$TTL" /></ttl>
        <xsl:for-each select="result">
          <item>
            <title><xsl:value-of select="title" /></title>
            <link><xsl:value-of select="path" /></link>
            <description><xsl:value-of select="body" /></description>
            <author><xsl:value-of select="author" /></author>
            <pubDate><xsl:value-of select="publisheddate" /></pubDate>
          </item>
        </xsl:for-each>
      </channel>
    </rss>
  </xsl:template>
</xsl:stylesheet>
